/*
 * Stand-in for SecUtils.dll. ValidDigitalSignFile checks the Authenticode signature embedded in a
 * PE file with OpenSSL: the PKCS#7 SignedData in the file's certificate table must verify with its
 * signer's certificate, the image digest it signs must match the file (everything except the
 * checksum, the certificate-table entry and the table itself), and, when given, signIss must be
 * the signer's subject (CN or O) and thumb the SHA-256 thumbprint of the signer's certificate.
 * There is no Windows trust store here, so the chain to a root is not checked. Answers 1 (true)
 * or 0 (false).
 */
#include <openssl/evp.h>
#include <openssl/objects.h>
#include <openssl/pkcs7.h>
#include <openssl/x509.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define WIN_CERT_TYPE_PKCS_SIGNED_DATA 2

static uint32_t u32(const unsigned char *p)
{
    return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

/* the content of the DER element at *p (advancing *p past it), or NULL */
static const unsigned char *der_next(const unsigned char **p, const unsigned char *end, int *tag, size_t *len)
{
    const unsigned char *q = *p;
    if (end - q < 2)
        return NULL;
    *tag = *q++;
    size_t l = *q++;
    if (l & 0x80) {
        int n = (int)(l & 0x7f);
        if (n == 0 || n > 4 || end - q < n)
            return NULL;
        for (l = 0; n > 0; n--)
            l = l << 8 | *q++;
    }
    if ((size_t)(end - q) < l)
        return NULL;
    *len = l;
    *p = q + l;
    return q;
}

/* the digest algorithm and digest in SpcIndirectDataContent ::= SEQUENCE {data, DigestInfo} */
static int signed_digest(const unsigned char *content, size_t len, const EVP_MD **md, const unsigned char **digest, size_t *digestLen)
{
    const unsigned char *p = content, *end = content + len, *sequence, *info, *algorithm, *oid;
    size_t l;
    int tag;
    if (!(sequence = der_next(&p, end, &tag, &l)) || tag != 0x30)
        return 0;
    p = sequence;
    end = sequence + l;
    if (!der_next(&p, end, &tag, &l) || !(info = der_next(&p, end, &tag, &l)) || tag != 0x30)
        return 0;
    /* DigestInfo ::= SEQUENCE {AlgorithmIdentifier, OCTET STRING} */
    p = info;
    end = info + l;
    if (!(algorithm = der_next(&p, end, &tag, &l)) || tag != 0x30)
        return 0;
    const unsigned char *q = algorithm;
    if (!(oid = der_next(&q, algorithm + l, &tag, &l)) || tag != 0x06 || l >= 128)
        return 0;
    const unsigned char *der = oid - 2;
    ASN1_OBJECT *object = d2i_ASN1_OBJECT(NULL, &der, (long)l + 2);
    *md = object ? EVP_get_digestbynid(OBJ_obj2nid(object)) : NULL;
    ASN1_OBJECT_free(object);
    *digest = der_next(&p, end, &tag, digestLen);
    return *md && *digest && tag == 0x04;
}

static int matches(X509 *signer, const char *signIss, const char *thumb)
{
    char cn[256] = { 0 }, o[256] = { 0 }, hex[EVP_MAX_MD_SIZE * 2 + 1] = { 0 };
    unsigned char md[EVP_MAX_MD_SIZE];
    unsigned int mdLen = 0;
    if (signIss && signIss[0]) {
        X509_NAME *subject = X509_get_subject_name(signer);
        X509_NAME_get_text_by_NID(subject, NID_commonName, cn, sizeof cn);
        X509_NAME_get_text_by_NID(subject, NID_organizationName, o, sizeof o);
        if (strcmp(signIss, cn) != 0 && strcmp(signIss, o) != 0)
            return 0;
    }
    if (thumb && thumb[0]) {
        X509_digest(signer, EVP_sha256(), md, &mdLen);
        for (unsigned int i = 0; i < mdLen; i++)
            sprintf(hex + i * 2, "%02x", md[i]);
        if (strcasecmp(thumb, hex) != 0)
            return 0;
    }
    return 1;
}

static int valid(const unsigned char *file, size_t size, const char *signIss, const char *thumb)
{
    if (size < 0x40 || file[0] != 'M' || file[1] != 'Z')
        return 0;
    size_t pe = u32(file + 0x3c), optional = pe + 24;
    if (optional + 2 > size || memcmp(file + pe, "PE\0\0", 4) != 0)
        return 0;
    int magic = file[optional] | file[optional + 1] << 8;
    size_t checksum = optional + 64, entry = optional + (magic == 0x20b ? 112 : 96) + 4 * 8;
    if (entry + 8 > size)
        return 0;
    size_t table = u32(file + entry), tableLen = u32(file + entry + 4);
    if (tableLen < 8 || table < entry + 8 || table + tableLen > size || (file[table + 6] | file[table + 7] << 8) != WIN_CERT_TYPE_PKCS_SIGNED_DATA)
        return 0;

    const unsigned char *der = file + table + 8;
    PKCS7 *p7 = d2i_PKCS7(NULL, &der, (long)(u32(file + table) - 8));
    if (!p7 || !PKCS7_type_is_signed(p7) || !p7->d.sign->contents->d.other || p7->d.sign->contents->d.other->type != V_ASN1_SEQUENCE) {
        PKCS7_free(p7);
        return 0;
    }
    ASN1_STRING *content = p7->d.sign->contents->d.other->value.sequence;
    const unsigned char *p = content->data, *inner, *digest;
    size_t innerLen = 0, digestLen = 0;
    const EVP_MD *md = NULL;
    int tag, ok = 0;
    STACK_OF(X509) *signers = NULL;
    BIO *data = NULL, *p7bio = NULL;
    inner = der_next(&p, content->data + content->length, &tag, &innerLen);
    if (inner && signed_digest(content->data, (size_t)content->length, &md, &digest, &digestLen)) {
        /* the image digest */
        unsigned char image[EVP_MAX_MD_SIZE];
        unsigned int imageLen = 0;
        EVP_MD_CTX *ctx = EVP_MD_CTX_new();
        ok = ctx && EVP_DigestInit_ex(ctx, md, NULL)
            && EVP_DigestUpdate(ctx, file, checksum)
            && EVP_DigestUpdate(ctx, file + checksum + 4, entry - checksum - 4)
            && EVP_DigestUpdate(ctx, file + entry + 8, table - entry - 8)
            && EVP_DigestUpdate(ctx, file + table + tableLen, size - table - tableLen)
            && EVP_DigestFinal_ex(ctx, image, &imageLen)
            && imageLen == digestLen && memcmp(image, digest, digestLen) == 0;
        EVP_MD_CTX_free(ctx);
    }
    if (ok) {
        /* the signature over the content (its DER without the outer SEQUENCE header) */
        signers = PKCS7_get0_signers(p7, NULL, 0);
        STACK_OF(PKCS7_SIGNER_INFO) *infos = PKCS7_get_signer_info(p7);
        data = BIO_new_mem_buf(inner, (int)innerLen);
        p7bio = data ? PKCS7_dataInit(p7, data) : NULL;
        char buffer[4096];
        while (p7bio && BIO_read(p7bio, buffer, sizeof buffer) > 0)
            ;
        ok = signers && sk_X509_num(signers) == 1 && infos && sk_PKCS7_SIGNER_INFO_num(infos) == 1 && p7bio
            && PKCS7_signatureVerify(p7bio, p7, sk_PKCS7_SIGNER_INFO_value(infos, 0), sk_X509_value(signers, 0)) == 1
            && matches(sk_X509_value(signers, 0), signIss, thumb);
    }
    if (p7bio)
        BIO_free_all(p7bio);
    else
        BIO_free(data);
    sk_X509_free(signers);
    PKCS7_free(p7);
    return ok;
}

int ValidDigitalSignFile(const char *fullName, const char *signIss, const char *thumb)
{
    FILE *f = fullName ? fopen(fullName, "rb") : NULL;
    if (!f)
        return 0;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *file = size > 0 ? malloc((size_t)size) : NULL;
    int ok = file && fread(file, 1, (size_t)size, f) == (size_t)size && valid(file, (size_t)size, signIss, thumb);
    fclose(f);
    free(file);
    return ok;
}
